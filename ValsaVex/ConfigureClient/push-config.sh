#!/bin/bash
# BATCH_FILEPATH of client activation: run after ConfigureClient added a company's connection string to
# the site's connectionStrings.config, to bring the configuration to the web servers. Here the one web
# server reads that file itself; touching Web.config makes the running site load it again.
touch "$(cd "$(dirname "$0")" && pwd)/../../TimesheetAppForm/src/TimesheetAppForm/Web.config"
